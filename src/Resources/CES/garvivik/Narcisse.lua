-- The critic's review of the painting he came to see.
function calculateLine(score)
  if score.originality >= 0.3 then
    return random.line({ "Audacieux et neuf. Toute la ville en parlera.", "Je n'ai jamais rien vu de pareil." })
  end
  return random.line({ "Correct. Le public aime, et moi aussi, à contrecœur.", "Cela suffira. Pour l'instant." })
end
